using System;
using System.Reflection;

namespace Aid.AgriBusNavi
{
	public static class AttributeUtility
	{
		/// <summary>
		/// インスタンスオブジェクトのプロパティを取得します。
		/// </summary>
		/// <typeparam name="T">属性</typeparam>
		/// <param name="instance"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static T GetPropertyAttribute<T>(object instance, string name) where T : Attribute
		{
			// A null instance throws NullReferenceException; the runtime type is searched, not the
			// declared one.
			return GetPropertyAttribute<T>(instance.GetType(), name);
		}

		/// <summary>
		/// タイプオブジェクトのプロパティを取得します。
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="type"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static T GetPropertyAttribute<T>(Type type, string name) where T : Attribute
		{
			// Only public properties are found; an unknown name returns null rather than throwing.
			var p_info = type.GetProperty(name);
			if (p_info == null)
			{
				return null;
			}

			var ret = p_info.GetCustomAttribute<T>();
			if (ret == null)
			{
				return null;
			}

			return ret;
		}
	}
}
