using System;
using Aid.Utility;

namespace Aid.ModularComponent
{
    /// <summary>
    /// モジュールの基底クラス
    /// </summary>
    public class Module : IModifiedDistinguishable
    {
        /// <summary>
        /// モジュールのキー（保存ファイル名にも使う）
        /// </summary>
        public string Key { get; set; } = Guid.NewGuid().ToString();

        public string Name { get; set; }

        /// <summary>
        /// 保存されていない変更があるか
        /// </summary>
        public virtual bool IsModified { get; set; } = true;

        /// <summary>
        /// 子モジュール
        /// </summary>
        public Module[] Children { get; set; } = new Module[0];
    }
}
