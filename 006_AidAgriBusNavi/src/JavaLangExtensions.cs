/*
 * Turns a Firestore document's Java-typed field map into plain .NET dictionaries, lists and
 * primitives that a JSON serializer can handle. ToDictionary walks each top-level field, opens
 * lists and maps one level deep and hands every leaf to ConvertToObject.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Android.Runtime;
using Firebase.Firestore;
using Firebase;
using Java.Lang;
using Java.Util;
using Java.Text;

namespace Aid.AgriBusNavi
{
	public static class JavaLangExtensions
	{
		public static IDictionary<string, object> ToDictionary(this IDictionary<string, Java.Lang.Object> map)
		{
			IDictionary<string, object> dictionary = new Dictionary<string, object>();
			foreach (string key in map.Keys)
			{
				Java.Lang.Object value = map[key];
				// Java maps also count as collections, which is why the map case is tested inside
				// this branch. Example: a field holding [{"lat":1.0,"lng":2.0}] becomes a List of
				// one Dictionary with lat 1.0 and lng 2.0.
				if (value is System.Collections.ICollection)
				{
					Java.Util.ArrayList array = new Java.Util.ArrayList((System.Collections.ICollection)value);
					List<object> objects = new List<object>();
					// Only the first element is checked; when it is a map, every element is read
					// as a map.
					if (array.Size() > 0 && array.Get(0) is JavaDictionary)
					{
						for (int i = 0; i < array.Size(); i++)
						{
							JavaDictionary<string, Java.Lang.Object> coords = new JavaDictionary<string, Java.Lang.Object>(array.Get(i).Handle, JniHandleOwnership.TransferLocalRef);
							Dictionary<string, object> dict2 = new Dictionary<string, object>();
							foreach (var coord in coords)
							{
								dict2.Add(coord.Key, ConvertToObject(coord.Value));
							}
							objects.Add(dict2);
						}
						dictionary.Add(key, objects);
					}
					else if (value is JavaDictionary)
					{
						JavaDictionary<string, Java.Lang.Object> coords = new JavaDictionary<string, Java.Lang.Object>(value.Handle, JniHandleOwnership.TransferLocalRef);
						Dictionary<string, object> dict = new Dictionary<string, object>();
						foreach (var coord in coords)
						{
							dict.Add(coord.Key, ConvertToObject(coord.Value));
						}
						dictionary.Add(key, dict);
					}
					else
					{
						List<object> objc = new List<object>();
						foreach (Java.Lang.Object obj in array.ToArray())
						{
							objc.Add(ConvertToObject(obj));
						}
						dictionary.Add(key, objc);
					}
				}
				else
				{
					dictionary.Add(key, ConvertToObject(value));
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Maps each listed Java type to its .NET counterpart. Dates and Timestamps become
		/// "yyyy/MM/dd HH:mm:ss" strings in the device's default time zone, references become their
		/// path, and blobs become byte arrays. Any type not matched here yields a bare new object.
		/// </summary>
		private static object ConvertToObject(Java.Lang.Object value)
		{
			object obj = new object();
			if (value is Java.Lang.Boolean)
			{
				obj = (value as Java.Lang.Boolean).BooleanValue();
			}
			else if (value is Long)
			{
				// Java Long is kept as a 64-bit long.
				obj = (value as Long).LongValue();
			}
			else if (value is Integer)
			{
				obj = (value as Integer).IntValue();
			}
			else if (value is Java.Lang.Double)
			{
				obj = (value as Java.Lang.Double).DoubleValue();
			}
			else if (value is Java.Lang.String)
			{
				obj = value.ToString();
			}
			else if (value is Date)
			{
				obj =  new Java.Text.SimpleDateFormat("yyyy/MM/dd HH:mm:ss", Locale.English).Format((Date)value);
			}
			else if (value is Firebase.Timestamp)
			{
				obj = new Java.Text.SimpleDateFormat("yyyy/MM/dd HH:mm:ss", Locale.English).Format(((Firebase.Timestamp)value).ToDate());
			}
			else if (value is Firebase.Firestore.DocumentReference)
			{
				obj = ((Firebase.Firestore.DocumentReference)value).Path;
			}
			else if (null == value)
			{
				// A null value fails every is test above, so it reaches this branch and stays
				// null.
				obj = null;
			}
			else if (value is Firebase.Firestore.Blob)
			{
				obj = ((Firebase.Firestore.Blob)value).ToBytes();
			}
			return obj;
		}
	}
}
