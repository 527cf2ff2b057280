/*
 * Looks up localized text among the Android string resources of a package, using a resource name
 * built from a prefix and a field.
 */
using System;
using Android.Content.Res;

namespace Aid.Utility
{
    /// <summary>
    /// 多国語対応用のクラス
    /// 
    /// Usage
    ///  ・名前の登録は ドメイン名_項目名 とする必要あり
    ///      例   "myapp.mycompany.example.com_Cancel"
    ///  
    ///      名前を登録するResource Fileは、この表において
    ///          "myapp.mycompany.example.com"
    ///      というタグを持っていること。項目名が一致するタグのvalueを返す。
    ///      一致するタグが見つからない場合はnameを返す。
    ///      
    ///  ・使用方法
    ///      LocalizationTable table = LocalizationTable.CreateFrom(Resources, PackageName);
    ///      textView.Text = table.GetValue("myapp", "Cancel");  →　myapp.myCompany.Example.com_Cancel　タグのvalueを返す
    /// </summary>
    public class LocalizationTable
    {
        public Android.Content.Res.Resources Resources { get; set; }
        public string PackageName { get; set; }
        /// <summary>
        /// The language is read from the current culture once, when the instance is created.
        /// </summary>
        public string LanguageName { get; } = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        public static LocalizationTable CreateFrom(Resources resources, string packageName)
        {
            var result = new LocalizationTable();
            result.Resources = resources;
            result.PackageName = packageName;
            return result;
        }

        /// <summary>
        /// For example, GetValue(" myapp ", "Cancel") looks up the string resource "myapp_Cancel".
        /// GetIdentifier returns 0 when there is no such resource, and then the trimmed-away name
        /// argument is returned, not the combined key. Resources must already be set, as CreateFrom
        /// does.
        /// </summary>
        public string GetValue(string name, string field)
        {
            var itemName = name.Trim() + "_" + field.Trim();
            var id = this.Resources.GetIdentifier(itemName, "string", this.PackageName);
            if (id > 0)
            {
                return this.Resources.GetString(id);
            }
            return name;           
        }
    }
}
