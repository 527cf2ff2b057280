/*
 * Reads the whole stream as text and parses it with GeoInfoModule.CreateFrom. A successful parse
 * comes back as a one-element list, and a null parse result is passed through as null.
 */
namespace Aid.GeoInfo {
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// TSVファイル（GeoInfoModule.ToString() の形式）からモジュールを取り込む
    /// </summary>
    public class TsvGeoInfoModuleFileHandler {
        /// <summary>
        /// ストリームからモジュールを読み込む。モジュールでなければ null
        /// </summary>
        public List<GeoInfoModule> Import(Stream stream) {
            string text;
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again after Import returns.
            using (var reader = new StreamReader(stream)) {
                text = reader.ReadToEnd();
            }
            var module = GeoInfoModule.CreateFrom(text);
            return module == null ? null : new List<GeoInfoModule> { module };
        }
    }
}
