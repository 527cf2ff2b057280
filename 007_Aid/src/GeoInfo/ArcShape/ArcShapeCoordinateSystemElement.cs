/*
 * Base type for coordinate system parts, providing one single-pass splitter for their bracketed
 * text. The text before the first opening bracket becomes the header, and the contents of the
 * outermost brackets are split at top-level commas. Nested elements are returned as raw text, and
 * each part's constructor calls this method again on them to decode them recursively.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Aid.GeoInfo.ArcShape
{
	public abstract class ArcShapeCoordinateSystemElement
	{
		#region メソッド

		/// <summary>
		/// 座標系情報をパースする
		/// </summary>
		/// <param name="projectionString">座標系情報を含む文字列</param>
		/// <param name="header">座標系のヘッダ情報(ex.PROJCS,GEOCCS...)</param>
		/// <param name="parameters">座標系情報</param>
		public static void DecodeArcShapeCoordinateSystemString(string projectionString, out string header, out string[] parameters)
		{
			// 初期化
			header = string.Empty;
			var strLength = projectionString.Length;
			var chars = projectionString.ToCharArray();
			var buffer = new StringBuilder();
			var values = new List<string>();
			// readingLevel is the bracket depth. isReadingComment is true between double quotes;
			// there brackets, commas and spaces are taken literally and the quotes are kept in the
			// buffer, which is why callers Trim('"').
			var readingLevel = 0;
			var isReadingComment = false;
			var isEndOfDecording = false;

			for (int i = 0; i < strLength; i++)
			{
				var ch = chars[i];
				switch (ch)
				{
					case ' ':
						// Spaces outside quotes are dropped at depths 0 and 1 and kept inside
						// nested elements, so a top-level value such as ' GEOGCS[...]' loses its
						// leading space.
						if (isReadingComment || readingLevel > 1)
						{
							buffer.Append(ch);
						}
						break;
					case '[':
						if (isReadingComment)
						{
							buffer.Append(ch);
						}
						else
						{
							// The first opening bracket ends the header. '[' and '(' are handled
							// the same way, so either one may close an element opened by the
							// other.
							if (readingLevel == 0)
							{
								header = buffer.ToString();
								buffer.Remove(0, buffer.Length);
							}
							else
							{
								buffer.Append(ch);
							}
							readingLevel++;
						}
						break;
					case '(':
						if (isReadingComment)
						{
							buffer.Append(ch);
						}
						else
						{
							if (readingLevel == 0)
							{
								header = buffer.ToString();
								buffer.Remove(0, buffer.Length);
							}
							else
							{
								buffer.Append(ch);
							}
							readingLevel++;
						}
						break;
					case ']':
						if (isReadingComment)
						{
							buffer.Append(ch);
						}
						else
						{
							// Closing the outermost bracket emits the last value and stops the
							// loop, so any text after it is ignored.
							readingLevel--;
							if (readingLevel <= 0)
							{
								values.Add(buffer.ToString());
								buffer.Remove(0, buffer.Length);
								isEndOfDecording = true;
							}
							else
							{
								buffer.Append(ch);
							}
						}
						break;
					case ')':
						if (isReadingComment)
						{
							buffer.Append(ch);
						}
						else
						{
							readingLevel--;
							if (readingLevel <= 0)
							{
								values.Add(buffer.ToString());
								buffer.Remove(0, buffer.Length);
								isEndOfDecording = true;
							}
							else
							{
								buffer.Append(ch);
							}
						}
						break;
					case ',':
						if (isReadingComment)
						{
							buffer.Append(ch);
						}
						else if (readingLevel == 1)
						{
							values.Add(buffer.ToString());
							buffer.Remove(0, buffer.Length);
						}
						else
						{
							buffer.Append(ch);
						}
						break;
					case '"':
						isReadingComment = !isReadingComment;
						buffer.Append(ch);
						break;
					default:
						buffer.Append(ch);
						break;
				}
				if (isEndOfDecording)
				{
					break;
				}
			}
			// With no opening bracket the header stays empty and no value is emitted, so an empty
			// array is returned.
			parameters = new string[values.Count];
			values.CopyTo(parameters);
		}

		#endregion
	}
}
