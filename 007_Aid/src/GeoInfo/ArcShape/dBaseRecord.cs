/*
 * Holds one dBase record as an array of field values and converts it to and from the fixed-width
 * bytes of a record. The byte constructor walks the descriptors in order and reads each field at a
 * running offset. Character, date and logical fields become strings, both numeric types become
 * decimal, and memo fields get a fixed message. Write reverses this, padding or cutting each value
 * to its descriptor length, so every field of a listed type takes exactly that many bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Aid.GeoInfo.ArcShape
{
  /// <summary>
  /// レコードを示します。
  /// </summary>
  [Serializable]
  public class dBaseRecord
  {
    private object[] m_Fields;

    /// <summary>
    /// フィールドの数を指定し初期化します。
    /// </summary>
    /// <param name="numberOfFields">フィールドの数</param>
    public dBaseRecord(int numberOfFields)
    {
      m_Fields = new object[numberOfFields];
    }

    /// <summary>
    /// レコード情報を初期化します。
    /// </summary>
    /// <param name="buffer">バッファー</param>
    /// <param name="bufferCursor">開始オフセット</param>
    /// <param name="fieldDescriptor">フィールド定義</param>
    public dBaseRecord(byte[] buffer, int bufferCursor, dBaseFieldDescriptor[] fieldDescriptor, System.Text.Decoder decoder)
    {
      m_Fields = new object[fieldDescriptor.Length];

      // The loop header adds each field's length to the cursor, so with lengths 10 and 8 the
      // second field starts 10 bytes after the first. A type not listed in the switch leaves its
      // slot null but still advances the cursor.
      for (int i = 0; i < fieldDescriptor.Length; bufferCursor += fieldDescriptor[i].Length, i++)
      {
        switch (fieldDescriptor[i].Type)
        {
          case dBaseFieldType.Character:
            m_Fields[i] = GetStringFromBuffer(buffer, bufferCursor, fieldDescriptor[i].Length, decoder);
            break;

          case dBaseFieldType.Date:
            m_Fields[i] = GetStringFromBuffer(buffer, bufferCursor, fieldDescriptor[i].Length, decoder);
            break;

          // Both numeric types are stored as text, so they are read through GetDecimalFromBuffer,
          // not decoded as binary.
          case dBaseFieldType.BinaryCodedDecimalNumeric:
            m_Fields[i] = GetDecimalFromBuffer(buffer, bufferCursor, fieldDescriptor[i].Length, decoder);
            break;

          case dBaseFieldType.FloatingPointBinaryNumeric:
            m_Fields[i] = GetDecimalFromBuffer(buffer, bufferCursor, fieldDescriptor[i].Length, decoder);
            break;

          case dBaseFieldType.Logical:
            m_Fields[i] = GetStringFromBuffer(buffer, bufferCursor, fieldDescriptor[i].Length, decoder);
            break;

          case dBaseFieldType.Memo:
            // No bytes are read for a memo field; the slot gets this fixed text instead.
            m_Fields[i] = "Memo型のフィールドは読み込みできません。";
            break;
        }
      }
    }

    /// <summary>
    /// フィールド情報を参照します。
    /// </summary>
    public object[] Fields
    {
      get { return m_Fields; }
    }

    internal int GetSize(dBaseFieldDescriptor[] fieldDescriptor, System.Text.Decoder decoder)
    {
      return 0;
    }

    /// <summary>
    /// 文字列を取得します。
    /// </summary>
    /// <param name="buffer">バッファー</param>
    /// <param name="bufferCursor">開始オフセット</param>
    /// <param name="length">文字列の長さ</param>
    /// <returns>文字列</returns>
    public string GetStringFromBuffer(byte[] buffer, int bufferCursor, byte length, System.Text.Decoder decoder)
    {
      // The char array is sized by the byte length, which is at least the number of characters
      // decoded. Two Shift_JIS characters in a 4-byte field leave two '\0' slots, which the Trim
      // removes. Space padding is kept.
      char[] chars = new char[length];
      decoder.GetChars(buffer, bufferCursor, length, chars, 0);
      return new string(chars).Trim((char)0x00);
    }

    /// <summary>
    /// 小数を取得します。
    /// </summary>
    /// <param name="buffer">バッファー</param>
    /// <param name="bufferCursor">開始オフセット</param>
    /// <param name="length">小数文字列の長さ</param>
    /// <param name="decoder">文字列デコーダー</param>
    /// <returns></returns>
    public decimal GetDecimalFromBuffer(byte[] buffer, int bufferCursor, byte length, System.Text.Decoder decoder)
    {
      // Trimming spaces lets a right-aligned value such as "  12.50" parse to 12.50. A blank
      // field, or text that is not a number, yields 0.
      string text = GetStringFromBuffer(buffer, bufferCursor, length, decoder).Trim();
      decimal result = default(decimal);
      if (false == string.IsNullOrEmpty(text))
      {
        try
        {
          result = System.Convert.ToDecimal(text, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
        }
      }
      return result;
    }

    /// <summary>
    /// Writes the value in the file's encoding at the field's fixed length: cut to whole characters
    /// that fit, and padded with spaces.
    /// </summary>
    private void WriteString(System.IO.StreamWriter writer, System.Text.Encoder encoder, string val, byte length)
    {
      // A null val throws NullReferenceException here.
      char[] chars = val.ToCharArray();
      int count = chars.Length;
      // Drops characters from the end until the encoded bytes fit, so only whole characters are
      // kept. "東京都" is 6 bytes in Shift_JIS; for a length of 5, two characters (4 bytes) remain.
      while (encoder.GetByteCount(chars, 0, count, false) > length)
      {
        count--;
      }
      // The buffer starts as all spaces and the encoded text overwrites its front, which produces
      // the trailing padding.
      byte[] bytes = Enumerable.Repeat((byte)' ', length).ToArray();
      encoder.GetBytes(chars, 0, count, bytes, 0, true);
      writer.Flush();
      writer.BaseStream.Write(bytes, 0, length);
    }

    /// <summary>
    /// 12.5 in a 6-byte field becomes "  12.5". A longer value is cut from the right by
    /// WriteString, so 1234567.89 in 6 bytes becomes "123456".
    /// </summary>
    private void WriteDecimal(System.IO.StreamWriter writer, System.Text.Encoder encoder, decimal val, byte length)
    {
      // Numbers are right-aligned in their field.
      WriteString(writer, encoder, val.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(length), length);
    }

    internal void Write(System.IO.StreamWriter writer, dBaseFieldDescriptor[] fieldDescriptor, System.Text.Encoder encoder)
    {
      // Expects at least one slot per descriptor. Text, date and logical slots must hold strings
      // and numeric slots boxed decimals; a null numeric value throws when unboxed.
      for (int i = 0; i < fieldDescriptor.Length; i++)
      {
        object val = m_Fields[i];
        // A field whose type is not listed in this switch writes no bytes.
        switch (fieldDescriptor[i].Type)
        {
          case dBaseFieldType.Character:
            // Every record writes the field at the descriptor's length, as the header states it.
            WriteString(writer, encoder, (string)val, fieldDescriptor[i].Length);
            break;

          case dBaseFieldType.Date:
            WriteString(writer, encoder, (string)val, fieldDescriptor[i].Length);
            break;

          case dBaseFieldType.BinaryCodedDecimalNumeric:
            WriteDecimal(writer, encoder, (decimal)val, fieldDescriptor[i].Length);
            break;

          case dBaseFieldType.FloatingPointBinaryNumeric:
            WriteDecimal(writer, encoder, (decimal)val, fieldDescriptor[i].Length);
            break;

          case dBaseFieldType.Logical:
            WriteString(writer, encoder, (string)val, fieldDescriptor[i].Length);
            break;

          case dBaseFieldType.Memo:
            // Memo fields are written as zero bytes at the descriptor's length, whatever the slot
            // holds.
            writer.Flush();
            writer.BaseStream.Write(new byte[fieldDescriptor[i].Length], 0, fieldDescriptor[i].Length);
            break;
        }
      }
    }
  }
}
