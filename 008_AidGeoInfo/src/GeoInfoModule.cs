/*
 * Pairs one shape with a key, name, caption and two timestamps, and converts to and from the
 * tab-indented text that TabSeparatedValuesHandler parses. ToString writes the type name, then a
 * General header row and value row, then the shape's own table indented one tab. CreateFrom
 * reverses this. It looks up the module type name, builds the first entry whose key resolves to a
 * Shape subtype, and copies the General values by column name. The modified flag covers module and
 * shape together.
 */
namespace Aid.GeoInfo {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Aid.ModularComponent;
    using Aid.Utility;
    using Aid.Utility.Common;

    /// <summary>
    /// 地図情報モジュール（形状と名前などの情報）
    /// Saved as tab-separated text: the module's general block followed by the shape's own text.
    /// </summary>
    public class GeoInfoModule : Module {
        private const string CrlfString = "\r\n";
        /// <summary>
        /// Used both as the section name and as the table key inside that section, which is why
        /// CreateFrom looks it up twice.
        /// </summary>
        private const string GeneralKey = "General";

        #region プロパティ
        /// <summary>
        /// 形状
        /// </summary>
        public Shape Shape { get; set; }

        /// <summary>
        /// 境界（ない場合はnull）
        /// </summary>
        public Polygon Boundary { get; set; }

        public string Caption { get; set; }

        public DateTime CreatedDateTime { get; set; } = DateTimeProxy.Now;

        public DateTime LastModifiedDateTime { get; set; } = DateTimeProxy.Now;

        /// <summary>
        /// モジュールか形状に保存されていない変更があるか
        /// </summary>
        public override bool IsModified {
            // The getter is true when either side has changes; the setter pushes the same value to
            // the shape, so clearing the flag after a save clears both.
            get { return base.IsModified || (Shape != null && Shape.IsModified); }
            set {
                base.IsModified = value;
                if (Shape != null) {
                    Shape.IsModified = value;
                }
            }
        }
        #endregion

        #region コンストラクタ
        public GeoInfoModule(Shape shape) {
            Shape = shape;
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// 文字列化
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder(GetType().FullName + CrlfString);
            sb.Append("\t" + GeneralKey + CrlfString);
            sb.Append("\t\tKey\tName\tCaption\tCreatedDateTime\tLastModifiedDateTime" + CrlfString);
            // Times are written as UTC text, and CreateFrom turns them back into local time.
            sb.Append("\t\t" + Key + "\t" + Name + "\t" + Caption + "\t" + UTCDateTime.ToUTCString(CreatedDateTime) + "\t" + UTCDateTime.ToUTCString(LastModifiedDateTime) + CrlfString);
            if (Shape != null) {
                // The "\t" header indents the shape's whole table one level, so it sits under the
                // module type name beside General.
                sb.Append(Shape.ToString("\t", true));
            }
            return sb.ToString();
        }

        /// <summary>
        /// ToString()の文字列からモジュールを作成する
        /// </summary>
        /// <param name="text">モジュールの文字列</param>
        /// <returns>モジュール、文字列がモジュールでない場合はnull</returns>
        public static GeoInfoModule CreateFrom(string text) {
            var topTable = TabSeparatedValuesHandler.DecodeTsvStringToRestore(text, 0);
            // Null for text that lacks this type's name at the top level, such as text from
            // another module type.
            if (!topTable.TryGetValue(typeof(GeoInfoModule).FullName, out object obj) || !(obj is Dictionary<string, object> moduleTable)) {
                return null;
            }

            Shape shape = null;
            foreach (var pair in moduleTable) {
                // General is skipped before Type.GetType, which gives null for names it cannot
                // resolve.
                Type shapeType = pair.Key == GeneralKey ? null : Type.GetType(pair.Key);
                if (shapeType != null && typeof(Shape).IsAssignableFrom(shapeType)) {
                    shape = (Shape)Activator.CreateInstance(shapeType);
                    // Restore reads the first table among the dictionary's values, so this one
                    // entry is wrapped on its own.
                    shape.Restore(new Dictionary<string, object> { { pair.Key, pair.Value } });
                    break;
                }
            }

            // A module is returned even when no shape entry was found, with Shape left null.
            var module = new GeoInfoModule(shape);
            if (moduleTable.TryGetValue(GeneralKey, out obj) && obj is Dictionary<string, object> generalTable
                && generalTable.TryGetValue(GeneralKey, out obj) && obj is List<object> list && list.Count >= 2) {
                string[] keys = (string[])list[0];
                string[] values = (string[])list[1];
                for (int i = 0; i < Math.Min(keys.Length, values.Length); i++) {
                    switch (keys[i]) {
                        case "Key":
                            module.Key = values[i];
                            break;
                        case "Name":
                            module.Name = values[i];
                            break;
                        case "Caption":
                            module.Caption = values[i];
                            break;
                        case "CreatedDateTime":
                            module.CreatedDateTime = UTCDateTime.ToLocalDateTimeOrDefault(values[i]);
                            break;
                        case "LastModifiedDateTime":
                            module.LastModifiedDateTime = UTCDateTime.ToLocalDateTimeOrDefault(values[i]);
                            break;
                    }
                }
            }
            return module;
        }
        #endregion
    }
}
