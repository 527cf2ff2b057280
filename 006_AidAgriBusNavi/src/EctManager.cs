/*
 * Keeps a string map from package names to values and persists it in the private app file
 * "ect.crp", passing every key and value through the EncryptString and DecryptString string
 * extensions. Init must be called with a Context before Get, Update or Delete is used, because
 * Load and Save both need it; Init loads the file into T. Update changes the map and rewrites the
 * whole file. Delete changes only the map in memory, so a removal reaches the file only at the
 * next Update. Each record is two lines, value then key, and its passphrase pair comes from a
 * counter that Save and Load must advance identically.
 */
using Android.Content;
using Android.Util;

using Aid.Utility;

using Microsoft.AppCenter.Crashes;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 機能制限通知で記憶したアプリを管理するクラス
    /// </summary>
    public class EctManager
    {
        #region Constant

        /// <summary>
        /// The file is opened by name in the app's private file storage.
        /// </summary>
        private const string Fn = "ect.crp"; // For External Counting and Timing

        #endregion

        #region Property

        /// <summary>
        /// C is null until Init sets it.
        /// </summary>
        private Context C { get; set; }

        /// <summary>
        /// 各アプリの現在時刻
        /// 
        /// Key：各アプリのパッケージ名
        /// Value：各アプリの現在時刻
        /// </summary>
        public Dictionary<string, string> T { get; } = new();

        #endregion

        #region Method

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EctManager()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="c">コンテキスト</param>
        public void Init(Context c)
        {
            this.C = c;

            this.Load();
        }

        /// <summary>
        /// 現在時刻を取得する
        /// </summary>
        /// <param name="k">各アプリのパッケージ名</param>
        /// <returns>現在時刻</returns>
        public string? Get(string k)
        {
            // Get returns null for a package name that is not in the map.
            if(this.T.ContainsKey(k))
            {
                return this.T[k];
            }

            return null;
        }

        /// <summary>
        /// 現在時刻を更新する
        /// </summary>
        /// <param name="k">各アプリのパッケージ名</param>
        /// <param name="v">現在時刻</param>
        public void Update(string k, string v)
        {
            // Update adds a new entry or replaces an existing one, then rewrites the whole file at
            // once.
            if(this.T.ContainsKey(k))
            {
                this.T[k] = v;
            }
            else
            {
                this.T.Add(k, v);
            }

            this.Save();
        }

        /// <summary>
        /// 現在時刻を削除する
        /// </summary>
        /// <param name="k">各アプリのパッケージ名</param>
        public void Delete(string k)
        {
            // The file is not rewritten here, so a deleted entry returns after a reload unless
            // Update runs first.
            if(this.T.ContainsKey(k))
            {
                this.T.Remove(k);
            }
        }

        /// <summary>
        /// 読込
        /// </summary>
        private void Load()
        {
            try
            {
                using(Stream s = this.C.OpenFileInput(Fn))
                {
                    using(TextReader reader = new StreamReader(s))
                    {
                        // The counter starts at 229 for the first record and rises by 15 per
                        // record. The first record uses 229 for pf1 and 237 for pf2, and the next
                        // record starts at 244.
                        int i = 229;
                        while(true)
                        {
                            string? vs = reader.ReadLine();
                            // Reading stops at the end of the file, or at a value line that has no
                            // key line after it.
                            if(vs == null)
                            {
                                break;
                            }
                            string? ks = reader.ReadLine();
                            if(ks == null)
                            {
                                break;
                            }

                            // 値→キーの順に記録されている。パスフレーズを生成して復号する。
                            string v = string.Empty;
                            string k = string.Empty;

                            // pf1 depends on the package name and the counter, while pf2 depends
                            // only on the counter. The steps must match Save exactly, or the
                            // record decrypts wrongly.
                            string pf1 = this.C.ApplicationInfo!.PackageName!.ToUpper().EncryptString(string.Format("A1420{0}{1}idA", i, "android_id").ToLower(), string.Format("chykhs{0}ch", i + 413).ToUpper()); i = i + 8;
                            string pf2 = string.Format("ysyk{0}{1}hmdy", i + 8101, "android_id").ToUpper().EncryptString(string.Format("Adi{0}0241A", i + 25).ToLower(), string.Format("hc{0}shkyhc", i + 423).ToUpper()); i = i + 7;
                            v = vs.DecryptString(pf1, pf2);
                            k = ks.DecryptString(pf1, pf2);

                            // A duplicate key makes Add throw. The catch then stops the read,
                            // keeps any entries already added, and empties the file.
                            this.T.Add(k, v);
                        }
                    }

                    s.Close();
                }
            }
            catch(System.Exception ex)
            {
                // A missing file is expected before the first Save and is not reported. Other
                // errors are logged and sent to Crashes.
                if(ex is Java.IO.FileNotFoundException == false)
                {
                    Log.Debug(this.GetType().Name, ex.Message);
                    Crashes.TrackError(ex);
                }

                try
                {
                    // Opening in Private mode truncates the file, so after any read error the file
                    // ends up empty.
                    using(Stream s = this.C.OpenFileOutput(Fn, FileCreationMode.Private))
                    {
                        s.Close();
                    }
                }
                catch(System.Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            try
            {
                using(Stream s = this.C.OpenFileOutput(Fn, FileCreationMode.Private))
                {
                    using(TextWriter writer = new StreamWriter(s))
                    {
                        int i = 229;
                        // Keys are written in the map's enumeration order, and the counter follows
                        // that order. Load reads the records back in the same order, which keeps
                        // each record paired with its passphrases.
                        var keys = this.T.Keys.ToList();
                        foreach(string key in keys)
                        {
                            if(key != null)
                            {
                                // 値→キーの順に、パスフレーズを生成して暗号化する。
                                string pf1 = this.C.ApplicationInfo!.PackageName!.ToUpper().EncryptString(string.Format("A1420{0}{1}idA", i, "android_id").ToLower(), string.Format("chykhs{0}ch", i + 413).ToUpper()); i = i + 8;
                                string pf2 = string.Format("ysyk{0}{1}hmdy", i + 8101, "android_id").ToUpper().EncryptString(string.Format("Adi{0}0241A", i + 25).ToLower(), string.Format("hc{0}shkyhc", i + 423).ToUpper()); i = i + 7;
                                // The value is written before the key, matching the order in which
                                // Load reads them.
                                writer.WriteLine(this.T[key].EncryptString(pf1, pf2));
                                writer.WriteLine(key.EncryptString(pf1, pf2));
                            }
                        }
                    }

                    s.Close();
                }
            }
            catch(System.Exception ex)
            {
                // Save failures are logged and reported but not rethrown, so T keeps the change
                // while the file may be stale.
                Log.Debug(this.GetType().Name, ex.Message);
                Crashes.TrackError(ex);
            }
        }

        #endregion
    }
}
