/*
 * Attaches an ORDER BY clause string to a table class and exposes it as Order.
 */
using System;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// テーブルから全項目を読み出すときの並び順（ORDER BY 句）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FetchOrderAttribute : Attribute
    {
        public string Order { get; private set; }

        public FetchOrderAttribute(string order)
        {
            Order = order;
        }
    }
}
